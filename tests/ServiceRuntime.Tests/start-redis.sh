#!/usr/bin/env bash
# Starts Debian's redis-server (apt-get install -y redis-server) on 127.0.0.1 for the Redis tests: TLS only, with a
# password, as the Redis client (022) requires. A self-signed certificate for 127.0.0.1 is made at run time with openssl
# and added to the machine's trusted certificates (update-ca-certificates, needs root), so that the client's TLS check
# passes as it does against a real server. Run it again to restart the server with a new certificate.
#   OBROTRO_REDIS_DIR       state folder (certificate, key, pid, log); default /tmp/obrotro-redis
#   OBROTRO_REDIS_PORT      TLS port; default 6380
#   OBROTRO_REDIS_PASSWORD  password (requirepass); default obrotro-redis-test
# The tests read the same three variables, with the same defaults.
set -euo pipefail

dir=${OBROTRO_REDIS_DIR:-/tmp/obrotro-redis}
port=${OBROTRO_REDIS_PORT:-6380}
password=${OBROTRO_REDIS_PASSWORD:-obrotro-redis-test}

mkdir -p "$dir"
chmod 700 "$dir"

# Stop the server this script started before, if it still runs.
if [ -f "$dir/redis.pid" ]; then
    pid=$(cat "$dir/redis.pid")
    if kill -0 "$pid" 2>/dev/null; then
        kill "$pid"
        for _ in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
    fi
fi

openssl req -x509 -newkey rsa:2048 -nodes -days 7 -subj "/CN=127.0.0.1" \
    -addext "subjectAltName=IP:127.0.0.1,DNS:localhost" \
    -addext "basicConstraints=critical,CA:FALSE" \
    -addext "keyUsage=critical,digitalSignature,keyEncipherment" \
    -addext "extendedKeyUsage=serverAuth" \
    -keyout "$dir/redis.key" -out "$dir/redis.crt" 2>/dev/null
chmod 600 "$dir/redis.key"

install -m 644 "$dir/redis.crt" /usr/local/share/ca-certificates/obrotro-redis-test.crt
update-ca-certificates >/dev/null 2>&1

redis-server --bind 127.0.0.1 --port 0 --tls-port "$port" \
    --tls-cert-file "$dir/redis.crt" --tls-key-file "$dir/redis.key" --tls-auth-clients no \
    --requirepass "$password" --save "" --appendonly no \
    --dir "$dir" --logfile "$dir/redis.log" --pidfile "$dir/redis.pid" --daemonize yes

for _ in $(seq 1 50); do
    if redis-cli --tls --cacert "$dir/redis.crt" -h 127.0.0.1 -p "$port" -a "$password" --no-auth-warning ping 2>/dev/null | grep -q PONG; then
        echo "redis-server is listening on 127.0.0.1:$port (TLS, password set)"
        exit 0
    fi
    sleep 0.2
done

echo "redis-server did not start; see $dir/redis.log" >&2
cat "$dir/redis.log" >&2 || true
exit 1
